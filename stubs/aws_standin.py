"""Stand-in for AWS (STS, SQS, S3): starts moto's server, the served package, on loopback and
creates the queue that the cloud stand-in's pharmacy configuration names and the bucket that
src/App.config's AWSBucketName names. Prints "ready" once both exist. The program reaches it
through AWS_ENDPOINT_URL (set by stubs/run)."""
import json
import os
import sys
import threading
import xml.etree.ElementTree as ElementTree

# moto's server needs flask_cors, which Debian's python3-flask-cors provides.
sys.path.append("/usr/lib/python3/dist-packages")
import boto3
from moto.server import ThreadedMotoServer

port = int(sys.argv[1]) if len(sys.argv) > 1 else 5511
root = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
with open(os.path.join(root, "stubs", "cloud-data", "pharmacy-config.json"), encoding="utf-8") as f:
    queue = json.load(f)["SQSAlpacaQueueName"]
settings = ElementTree.parse(os.path.join(root, "src", "App.config")).getroot()
bucket = settings.find("appSettings/add[@key='AWSBucketName']").get("value")

ThreadedMotoServer(ip_address="127.0.0.1", port=port, verbose=False).start()
endpoint = dict(endpoint_url=f"http://127.0.0.1:{port}", region_name="us-east-1",
                aws_access_key_id="stand-in", aws_secret_access_key="stand-in")
boto3.client("sqs", **endpoint).create_queue(QueueName=queue)
boto3.client("s3", **endpoint).create_bucket(Bucket=bucket)
print(f"ready: AWS stand-in on 127.0.0.1:{port}, queue {queue}, bucket {bucket}", flush=True)
threading.Event().wait()
